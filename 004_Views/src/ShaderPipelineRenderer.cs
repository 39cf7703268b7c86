/*
 * Draws many copies of one circle mesh in a single instanced call, colouring them through a 1D
 * colour-ramp texture. Initialize(Device) compiles both shaders and builds the input layout, the
 * two constant buffers and the circle geometry. SetInstances, SetColorRamp, SetTransform and
 * UpdateViewSize then supply per-instance data, colours, the transform and the view size. Render
 * binds all of this and draws, so it must run after Initialize.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;
using Color = System.Windows.Media.Color;

internal sealed class ShaderPipelineRenderer : IDeviceResource
{
	private VertexShader vertexShader;

	private PixelShader pixelShader;

	private InputLayout inputLayout;

	private Buffer vertexBuffer;

	private Buffer indexBuffer;

	private Buffer instanceBuffer;

	private Buffer transformBuffer;

	/// <summary>
	/// The transform is kept on the CPU and copied into transformBuffer on every draw, so
	/// SetTransform takes effect at the next draw.
	/// </summary>
	private SpriteTransform transform;

	private Buffer viewSizeBuffer;

	private Size2D viewSize;

	private Texture1D colorRampTexture;

	private ShaderResourceView colorRampView;

	private SamplerState sampler;

	private Device device;

	private int instanceCount;

	private int indexCount;

	public void Initialize(Device device)
	{
		try
		{
			this.device = device;
			transform = new SpriteTransform { WorldMatrix = Matrix.Identity };
			// The same shader source is compiled twice, once for the vertex stage and once for the
			// pixel stage, with entry points and profiles taken from the resource table.
			string source = Views.ShaderSourceLoader.Load(ResourceStringLoader.GetString(535849578));
			using (CompilationResult vertexResult = ShaderBytecode.Compile(source, ResourceStringLoader.GetString(535852432), ResourceStringLoader.GetString(535852441), ShaderFlags.None, EffectFlags.None, ResourceStringLoader.GetString(535852426)))
			{
				vertexShader = new VertexShader(this.device, vertexResult);
				// Slot 0 carries per-vertex data, one float4 per mesh vertex. Slot 1 steps once
				// per instance and reads a float4 at byte 0 and floats at bytes 16 and 20, so
				// LayeredQuadVertex must keep that layout.
				inputLayout = new InputLayout(this.device, ShaderSignature.GetInputSignature(vertexResult), new InputElement[]
				{
					new InputElement(ResourceStringLoader.GetString(535852476), 0, SharpDX.DXGI.Format.R32G32B32A32_Float, 0, 0, InputClassification.PerVertexData, 0),
					new InputElement(ResourceStringLoader.GetString(535849942), 0, SharpDX.DXGI.Format.R32G32B32A32_Float, 0, 1, InputClassification.PerInstanceData, 1),
					new InputElement(ResourceStringLoader.GetString(535849942), 1, SharpDX.DXGI.Format.R32_Float, 16, 1, InputClassification.PerInstanceData, 1),
					new InputElement(ResourceStringLoader.GetString(535849942), 2, SharpDX.DXGI.Format.R32_Float, 20, 1, InputClassification.PerInstanceData, 1)
				});
			}
			using (CompilationResult pixelResult = ShaderBytecode.Compile(source, ResourceStringLoader.GetString(535852033), ResourceStringLoader.GetString(535852382), ShaderFlags.None, EffectFlags.None, ResourceStringLoader.GetString(535852426)))
			{
				pixelShader = new PixelShader(this.device, pixelResult);
			}
			// These buffers have no CPU access and are filled with UpdateSubresource.
			transformBuffer = new Buffer(this.device, Utilities.SizeOf<TransformConstants>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
			viewSizeBuffer = new Buffer(this.device, Utilities.SizeOf<Size2D>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
			CreateCircleBuffers();
		}
		catch (Exception ex)
		{
			// Any failure during setup is shown with its stack trace and closes the main window.
			MessageBox.Show(ex.Message + ResourceStringLoader.GetString(535854636) + ex.StackTrace);
			Application.Current.MainWindow.Close();
		}
	}

	public void Release()
	{
		Direct3DRenderer.DisposeAndReplace(ref instanceBuffer, null);
		Direct3DRenderer.DisposeAndReplace(ref sampler, null);
		Direct3DRenderer.DisposeAndReplace(ref colorRampView, null);
		Direct3DRenderer.DisposeAndReplace(ref colorRampTexture, null);
		Direct3DRenderer.DisposeAndReplace(ref indexBuffer, null);
		Direct3DRenderer.DisposeAndReplace(ref vertexBuffer, null);
		Direct3DRenderer.DisposeAndReplace(ref viewSizeBuffer, null);
		Direct3DRenderer.DisposeAndReplace(ref transformBuffer, null);
		Direct3DRenderer.DisposeAndReplace(ref pixelShader, null);
		Direct3DRenderer.DisposeAndReplace(ref inputLayout, null);
		Direct3DRenderer.DisposeAndReplace(ref vertexShader, null);
	}

	/// <summary>
	/// Binds layout, shaders, constant buffers, both vertex streams, the 32-bit index buffer, the
	/// ramp texture and the sampler, then uploads the transform. It draws indexCount indices for
	/// each of instanceCount instances, so 1,000 instances repeat the whole mesh 1,000 times.
	/// </summary>
	public void Render()
	{
		DeviceContext context = device.ImmediateContext;
		context.InputAssembler.InputLayout = inputLayout;
		context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
		context.VertexShader.Set(vertexShader);
		context.PixelShader.Set(pixelShader);
		context.VertexShader.SetConstantBuffer(0, transformBuffer);
		context.PixelShader.SetConstantBuffer(1, viewSizeBuffer);
		// Strides come from the sizes of QuadVertex and LayeredQuadVertex, so the buffers must hold
		// those types.
		context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, Utilities.SizeOf<QuadVertex>(), 0));
		context.InputAssembler.SetVertexBuffers(1, new VertexBufferBinding(instanceBuffer, Utilities.SizeOf<LayeredQuadVertex>(), 0));
		context.InputAssembler.SetIndexBuffer(indexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);
		context.PixelShader.SetShaderResource(0, colorRampView);
		context.PixelShader.SetSampler(0, sampler);
		context.UpdateSubresource(ref transform, transformBuffer);
		context.DrawIndexedInstanced(indexCount, instanceCount, 0, 0, 0);
	}

	internal void UpdateViewSize(float width, float height)
	{
		viewSize.Width = width;
		viewSize.Height = height;
		device.ImmediateContext.UpdateSubresource(ref viewSize, viewSizeBuffer);
	}

	public void SetTransform(float scaleX, float scaleY, float offsetX, float offsetY, float width, float height)
	{
		transform.SetTransforms(scaleX, scaleY, offsetX, offsetY, width, height);
	}

	/// <summary>
	/// instanceCount follows the array length, so the next draw repeats the mesh once per element.
	/// </summary>
	internal void SetInstances(LayeredQuadVertex[] instances)
	{
		Direct3DRenderer.DisposeAndReplace(ref instanceBuffer, Buffer.Create(device, BindFlags.VertexBuffer, instances, 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None, 0));
		instanceCount = instances.Length;
	}

	/// <summary>
	/// Builds the circle mesh once. Its indices are 32-bit, matching the R32_UInt format bound at
	/// draw time.
	/// </summary>
	private void CreateCircleBuffers()
	{
		List<QuadVertex> vertices;
		List<uint> indices;
		CircleMeshBuilder.BuildCircleMesh(out vertices, out indices, 1f, 15u);
		vertexBuffer = Buffer.Create(device, BindFlags.VertexBuffer, vertices.ToArray(), 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
		indexBuffer = Buffer.Create(device, BindFlags.IndexBuffer, indices.ToArray(), 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
		indexCount = indices.Count;
	}

	/// <summary>
	/// Writes each colour as four bytes in R, G, B, A order to match R8G8B8A8_UNorm, so 256 colours
	/// give a 1,024-byte stream and a 256-texel texture.
	/// </summary>
	internal void SetColorRamp(Color[] colors)
	{
		DisposableHelper.DisposeIfNotNull(ref colorRampView);
		DisposableHelper.DisposeIfNotNull(ref colorRampTexture);
		DisposableHelper.DisposeIfNotNull(ref sampler);
		DataStream stream = new DataStream(colors.Length * 4, true, true);
		foreach (Color color in colors)
		{
			stream.Write(color.R);
			stream.Write(color.G);
			stream.Write(color.B);
			stream.Write(color.A);
		}
		colorRampTexture = new Texture1D(device, new Texture1DDescription
		{
			Width = colors.Length,
			MipLevels = 1,
			Format = SharpDX.DXGI.Format.R8G8B8A8_UNorm,
			BindFlags = BindFlags.ShaderResource,
			Usage = ResourceUsage.Default,
			CpuAccessFlags = CpuAccessFlags.None,
			OptionFlags = ResourceOptionFlags.None,
			ArraySize = 1
		}, new DataStream[] { stream });
		stream.Dispose();
		colorRampView = new ShaderResourceView(device, colorRampTexture);
		// Clamp addressing makes lookups below 0 or above 1 return the first or last colour, and
		// linear filtering blends neighbouring entries.
		sampler = new SamplerState(device, new SamplerStateDescription
		{
			AddressU = TextureAddressMode.Clamp,
			AddressV = TextureAddressMode.Clamp,
			AddressW = TextureAddressMode.Clamp,
			BorderColor = new Color4(0f, 0f, 0f, 0f),
			ComparisonFunction = Comparison.Never,
			Filter = Filter.MinMagMipLinear,
			MaximumAnisotropy = 16,
			MaximumLod = float.MaxValue,
			MinimumLod = 0f,
			MipLodBias = 0f
		});
	}
}
